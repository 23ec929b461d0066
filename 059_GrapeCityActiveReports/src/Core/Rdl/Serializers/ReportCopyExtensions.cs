/*
 * Copies every report-level property and collection from one Report onto another, and upgrades a
 * report by copying it into a new Report and running the item transformer on that copy. CopyFrom
 * overwrites scalar properties and replaces each collection's contents. UpgradeReport relies on it
 * to build the copy before transforming it.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rdl.Tools.ReportUpgrade;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal static class ReportCopyExtensions
    {
        /// <summary>
        /// Copies all properties and collections from report to pageReport
        /// </summary>
        /// <param name="pageReport"></param>
        /// <param name="report"></param>
        internal static void CopyFrom(this Report pageReport, Report report)
        {
            // Both reports are required. There is no partial copy; the method fails before
            // changing anything.
            if (pageReport == null)
                throw new ArgumentNullException(nameof(pageReport));
            if (report == null)
                throw new ArgumentNullException(nameof(report));

            pageReport.Author = report.Author;
            pageReport.AutoRefresh = report.AutoRefresh;
            // Each collection is emptied before it is filled. Items the target already held do not
            // survive, and the target ends with the same items in the same order as the source.
            pageReport.ReportSections.Clear();
            pageReport.ReportSections.AddRange(report.ReportSections);
            pageReport.Body = report.Body;
            pageReport.BottomMargin = report.BottomMargin;
            pageReport.Classes.Clear();
            pageReport.Classes.AddRange(report.Classes);
            pageReport.Code = report.Code;
            pageReport.CodeModules.Clear();
            // Code modules are added one at a time in source order. Embedded images, report
            // parameters and themes below are copied the same way.
            foreach (string codeModule in report.CodeModules)
                pageReport.CodeModules.Add(codeModule);
            pageReport.CollateBy = report.CollateBy;
            pageReport.ConsumeContainerWhitespace = report.ConsumeContainerWhitespace;
            pageReport.Custom = report.Custom;
            pageReport.CustomProperties.Clear();
            pageReport.CustomProperties.AddRange(report.CustomProperties);
            pageReport.DataElementName = report.DataElementName;
            pageReport.DataElementStyle = report.DataElementStyle;
            pageReport.DataSchema = report.DataSchema;
            pageReport.DataSets.Clear();
            pageReport.DataSets.AddRange(report.DataSets);
            pageReport.DataSources.Clear();
            pageReport.DataSources.AddRange(report.DataSources);
            pageReport.DataTransform = report.DataTransform;
            pageReport.Description = report.Description;
            // The target keeps its own DocumentMap object. Only its source, numbering style and
            // levels are overwritten, unlike Body or PageHeader, which are assigned directly.
            pageReport.DocumentMap.Source = report.DocumentMap.Source;
            pageReport.DocumentMap.NumberingStyle = report.DocumentMap.NumberingStyle;
            pageReport.DocumentMap.Levels.Clear();
            pageReport.DocumentMap.Levels.AddRange(report.DocumentMap.Levels);
            pageReport.EmbeddedImages.Clear();
            foreach (EmbeddedImage embeddedImage in report.EmbeddedImages)
                pageReport.EmbeddedImages.Add(embeddedImage);
            pageReport.EmbeddedStyleSheets.Clear();
            pageReport.EmbeddedStyleSheets.AddRange(report.EmbeddedStyleSheets);
            pageReport.InteractiveHeight = report.InteractiveHeight;
            pageReport.InteractiveWidth = report.InteractiveWidth;
            // A null language on the source keeps the target's current language, so it is never
            // cleared to null. Every other property, including null ones, is copied as is.
            pageReport.Language = report.Language ?? pageReport.Language;
            pageReport.Layers.Clear();
            pageReport.Layers.AddRange(report.Layers);
            pageReport.LeftMargin = report.LeftMargin;
            pageReport.MasterReport = report.MasterReport;
            pageReport.Name = report.Name;
            pageReport.PageFooter = report.PageFooter;
            pageReport.PageHeader = report.PageHeader;
            pageReport.PageHeight = report.PageHeight;
            pageReport.PageWidth = report.PageWidth;
            pageReport.PaperOrientation = report.PaperOrientation;
            pageReport.ReportParameters.Clear();
            foreach (ReportParameter reportParameter in report.ReportParameters)
                pageReport.ReportParameters.Add(reportParameter);
            pageReport.RightMargin = report.RightMargin;
            pageReport.StartPageNumber = report.StartPageNumber;
            pageReport.StyleSheetSource = report.StyleSheetSource;
            pageReport.StyleSheetValue = report.StyleSheetValue;
            pageReport.Themes.Clear();
            foreach (var theme in report.Themes)
                pageReport.Themes.Add(theme);
            pageReport.TopMargin = report.TopMargin;
            pageReport.Width = report.Width;
        }

        /// <summary>
        /// Builds a fresh Report, copies the given report into it, and returns the transformer's
        /// result for that copy. The given report itself is not passed to the transformer.
        /// </summary>
        internal static TransformationInfoEntry[] UpgradeReport(this Report report)
        {
            if (report == null)
                throw new ArgumentNullException(nameof(report));
            Report pageReport = new Report();
            pageReport.CopyFrom(report);

            return ReportItemsTransformer.Transform(pageReport);
        }
    }
}
