/*
 * Converts a Crystal Reports area into a page-report band: each section's height is added to the
 * band, and each report object in the section becomes a report item through
 * CrystalObjectConverter. Derived builders must set bandModel and the other protected fields
 * before calling BuildBand, since it dereferences bandModel and hands the logger and field map to
 * the converter. Objects that cannot be converted are replaced or dropped, and a warning naming
 * the object kind is logged through importContext.
 */
namespace GrapeCity.ActiveReports.Imports.Crystal.Internal
{
    using Length = GrapeCity.ActiveReports.PageReportModel.Length;
    using AssemblyResources = GrapeCity.ActiveReports.Imports.Crystal.AssemblyResources;
    using CrystalDecisions.CrystalReports.Engine;
    using CrystalDecisions.Shared;
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>
    /// Defines a crystal report band. It is the base class of the other bands it has the <i>report</i> instance and define create sub items method.
    /// </summary>
    internal abstract class BandBuilderBase
    {
        /// <summary>
        /// The <see cref="PageReport"/> instance.
        /// </summary>
        protected PageReport pageReport;

        /// <summary>
        /// The working <see cref="ReportDocument"/> instance.
        /// </summary>
        protected ReportDocument reportDocument;

        /// <summary>
        /// The band <see cref="ReportBand"/> instance.
        /// </summary>
        protected ReportBand bandModel;

        /// <summary>
        /// The import logger.
        /// </summary>
        protected ImportLogger importContext;

        /// <summary>
        /// The field name map.
        /// </summary>
        protected Dictionary<string, string> fieldMap;

        /// <summary>
        /// Whether the report being built is a nested subreport.
        /// </summary>
        protected bool isNestedSubreport;

        /// <summary>
        /// Build the band.
        /// </summary>
        /// <param name="area">The crystal area that will be converted.</param>
        public virtual void BuildBand(Area area)
        {
            // Sections are stacked in order, each one's height added to the band, so the band ends
            // as tall as its starting height plus all sections together.
            foreach (Section section in area.Sections)
            {
                Length lastSectionHeight = bandModel.Height;
                // Section.Height is in twips; for example, 1440 twips becomes 1in.
                bandModel.Height += Length.FromTwips(section.Height, Length.Unit.Inches);
                var reportItems = bandModel.ReportItems;
                // With several sections, each gets its own Container placed at the band height
                // before that section was added, and its objects go inside it. For example,
                // sections of 1440 and 720 twips in a band starting at 0in give containers at 0in
                // (1in tall) and at 1in (0.5in tall). With a single section, objects go straight
                // into the band.
                if (area.Sections.Count > 1)
                {
                    PageReportModel.Container container = new PageReportModel.Container();
                    container.Name = section.Name;
                    container.Top = lastSectionHeight;
                    container.Height = Length.FromTwips(section.Height, Length.Unit.Inches);
                    // The section's background color is turned into an HTML color string and set
                    // as an expression on the container's style.
                    container.Style.BackgroundColor = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(ColorTranslator.ToHtml(section.SectionFormat.BackgroundColor));
                    reportItems.Add(container);
                    reportItems = container.ReportItems;
                }
                AddAreaReportObjects(section, reportItems);
            }
        }

        /// <summary>
        /// Gets the band.
        /// </summary>
        public ReportBand Band
        {
            get
            {
                return bandModel;
            }
        }

        /// <summary>
        /// Converts each report object according to its Kind and adds every non-null result to the
        /// given collection, in section order.
        /// </summary>
        private void AddAreaReportObjects(Section section, PageReportModel.ReportItemCollection reportItemCollections)
        {
            for (short objectCount = 0; objectCount < section.ReportObjects.Count; objectCount++)
            {
                var currentObject = section.ReportObjects[objectCount];
                PageReportModel.ReportItem newReportItem = null;
                // A fresh converter is made for each object, all of them sharing the same logger
                // and field map.
                CrystalObjectConverter converter = new CrystalObjectConverter(importContext, fieldMap);
                switch (currentObject.Kind)
                {
                    case ReportObjectKind.FieldObject:
                        newReportItem = converter.CreateTextbox(currentObject as FieldObject);
                        break;
                    case ReportObjectKind.TextObject:
                    // Field heading objects fall through to the TextObject conversion.
                    case ReportObjectKind.FieldHeadingObject:
                        newReportItem = converter.CreateTextbox(currentObject as TextObject);
                        break;
                    case ReportObjectKind.BoxObject:
                        newReportItem = converter.CreateRectangle(currentObject as BoxObject);
                        break;
                    case ReportObjectKind.LineObject:
                        newReportItem = converter.CreateLine(currentObject as LineObject);
                        break;
                    case ReportObjectKind.ChartObject:
                        newReportItem = converter.CreateDvChart(currentObject as ChartObject);
                        break;
                    case ReportObjectKind.CrossTabObject:
                        newReportItem = converter.CreateTablix(currentObject as CrossTabObject);
                        break;
                    case ReportObjectKind.PictureObject:
                        // A main report passes its file path to the image conversion, while a
                        // subreport passes an empty string; objectCount, the object's index within
                        // the section, is passed too.
                        newReportItem = converter.CreateImage(currentObject as PictureObject, pageReport, reportDocument.IsSubreport ? string.Empty : reportDocument.FilePath, objectCount);
                        break;
                    case ReportObjectKind.SubreportObject:
                        SubreportObject subreportObject = currentObject as SubreportObject;
                        newReportItem = converter.CreateSubreport(subreportObject, isNestedSubreport);
                        // A null subreport result is logged as not imported and adds nothing; a
                        // TextBox result is kept but logged as replaced.
                        if (newReportItem == null)
                        {
                            OutputInvalidSubreportMessage(currentObject.Kind);
                        }
                        else if (newReportItem is PageReportModel.TextBox)
                        {
                            OutputUnsupportedReportItemMessage(currentObject.Kind);
                        }
                        break;
                    default:
                        // unsuppported report item
                        newReportItem = converter.CreateUnsupportedRectangle(currentObject);
                        OutputUnsupportedReportItemMessage(currentObject.Kind);
                        break;
                }
                if (newReportItem != null)
                {
                    reportItemCollections.Add(newReportItem);
                }
            }
        }

        /// <summary>
        /// Logs a warning from the ControlTypeNotImported resource format, with the object kind
        /// filled in.
        /// </summary>
        private void OutputInvalidSubreportMessage(ReportObjectKind kind)
        {
            importContext.LogImportMessage(MessageSeverity.Warning, string.Format(AssemblyResources.CrystalReportsImportResources.ControlTypeNotImported, kind.ToString()));
        }

        private void OutputUnsupportedReportItemMessage(ReportObjectKind kind)
        {
            // Uses the ControlTypeReplacedWhileImporting format, for objects that were imported as
            // a substitute item.
            importContext.LogImportMessage(MessageSeverity.Warning, string.Format(AssemblyResources.CrystalReportsImportResources.ControlTypeReplacedWhileImporting, kind.ToString()));
        }
    }
}
