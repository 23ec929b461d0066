using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Helpers
{
    /// <summary>
    /// Defines helper methods to work with reports.
    /// </summary>
    internal static class ReportHelpers
    {
        /// <summary>
        /// Calculates report workspace width.
        /// </summary>
        /// <param name="report">The report to calculate workspace width for.</param>
        internal static Length CalculateReportWorkspaceWidth(Report report)
        {
            // Reports without a FixedPage use the first section's width; such a report must have
            // at least one section.
            var fixedPage = GetFixedPage(report);
            if (fixedPage == null)
                return report.ReportSections[0].Width; //to use for legacy rdl page reports
            if (fixedPage.Pages.Count <= 0)
                return new Length(0, Length.Unit.Inches);
            var page = fixedPage.Pages[0];
            return page.Width - page.LeftMargin - page.RightMargin;
        }

        /// <summary>
        /// Calculates report workspace width.
        /// </summary>
        /// <param name="pageSettings">The page settings to calculate workspace width for.</param>
        internal static Length CalculateReportWorkspaceWidth(ViewModels.PageSettings pageSettings)
        {
            if (pageSettings?.PaperSize == null)
                return new Length(0, Length.Unit.Inches);
            // Margins are raw numbers wrapped in Length, while paper size is already a Length.
            return pageSettings.PaperSize.Width - new Length(pageSettings.MarginValue.Left + pageSettings.MarginValue.Right, Length.Unit.Inches);
        }

        /// <summary>
        /// Gets the page top margin.
        /// </summary>
        /// <param name="report">The <see cref="Report"/> to get top margin for.</param>
        internal static Length GetReportTopMargin(Report report)
        {
            var fixedPage = GetFixedPage(report);
            if (fixedPage == null)
                return report.ReportSections[0].Page.TopMargin; //to use for legacy rdl page reports
            if (fixedPage.Pages.Count <= 0)
                return new Length(0, Length.Unit.Inches);
            return fixedPage.Pages[0].TopMargin;
        }

        /// <summary>
        /// Gets the page top margin.
        /// </summary>
        /// <param name="pageSettings">The <see cref="ViewModels.PageSettings"/> to get top margin for.</param>
        internal static Length GetReportTopMargin(ViewModels.PageSettings pageSettings)
        {
            if (pageSettings == null)
                return new Length(0, Length.Unit.Inches);
            return new Length(pageSettings.MarginValue.Top, Length.Unit.Inches);
        }

        /// <summary>
        /// Gets the page left margin.
        /// </summary>
        /// <param name="report">The <see cref="Report"/> to get left margin for.</param>
        internal static Length GetReportLeftMargin(Report report)
        {
            var fixedPage = GetFixedPage(report);
            if (fixedPage == null)
                return report.ReportSections[0].Page.LeftMargin; //to use for legacy rdl page reports
            // An empty fixed page gives Length.Empty here, while the width and height methods
            // return a zero length instead.
            if (fixedPage.Pages.Count <= 0)
                return Length.Empty;
            return fixedPage.Pages[0].LeftMargin;
        }

        /// <summary>
        /// Gets the page left margin.
        /// </summary>
        /// <param name="pageSettings">The <see cref="ViewModels.PageSettings"/> to get left margin for.</param>
        internal static Length GetReportLeftMargin(ViewModels.PageSettings pageSettings)
        {
            if (pageSettings == null)
                return Length.Empty;
            return new Length(pageSettings.MarginValue.Left, Length.Unit.Inches);
        }

        /// <summary>
        /// Calculates report workspace height.
        /// </summary>
        /// <param name="report">The report to calculate workspace height for.</param>
        internal static Length CalculateReportWorkspaceHeight(Report report)
        {
            var fixedPage = GetFixedPage(report);
            if(fixedPage == null)
                return report.ReportSections[0].Body.Height; //to use for legacy rdl page reports
            if (fixedPage.Pages.Count <= 0)
                return new Length(0, Length.Unit.Inches);
            var page = fixedPage.Pages[0];
            // The height sums both margins before subtracting: an 11in page with 1in margins top
            // and bottom leaves 9in.
            return page.Height - (page.TopMargin + page.BottomMargin);
        }

        /// <summary>
        /// Calculates report workspace height.
        /// </summary>
        /// <param name="pageSettings">The <see cref="ViewModels.PageSettings"/> to calculate workspace height.</param>
        internal static Length CalculateReportWorkspaceHeight(ViewModels.PageSettings pageSettings)
        {
            if (pageSettings?.PaperSize == null)
                return new Length(0, Length.Unit.Inches);
            return pageSettings.PaperSize.Height - new Length(pageSettings.MarginValue.Top + pageSettings.MarginValue.Bottom, Length.Unit.Inches);
        }

        /// <summary>
        /// Gets the first FixedPage component of the specified report.
        /// </summary>
        /// <param name="report">The report to get the first <see cref="FixedPage"/> from.</param>
        /// <returns>The first <see cref="FixedPage"/> or null if there are no pages in the report.</returns>
        internal static FixedPage GetFixedPage(Report report)
        {
            // Only a FixedPage placed directly in the body counts; a report without a body gives
            // null.
            return report.Body?.ReportItems?.FirstOrDefault(x => x is FixedPage) as FixedPage;
        }

        internal static void AddReportItemToReportBody(this Report report, ReportItem reportItem)
        {
            var fixedPage = GetFixedPage(report);
            if (fixedPage == null)
            {
                // Multi-section reports receive every added item in the first section.
                AddComponentToMultiSectionReport(reportItem, report.ReportSections[0].Body, report);
                return;
            } //to use for legacy rdl page reports
            // A fixed page with no pages drops the item without any error.
            if (fixedPage.Pages.Count <= 0)
                return;
            fixedPage.Pages[0].ReportItems.Add(reportItem);
        }

        internal static void AddComponentToMultiSectionReport(ReportItem component, Body body, Report report)
        {
            if (body == null)
                throw new ArgumentNullException(nameof(body));
            if (component == null)
                throw new ArgumentNullException(nameof(component));
            if (report == null)
                throw new ArgumentNullException(nameof(report));
            ReportItemCollection reportItems = null;
            if (!string.IsNullOrWhiteSpace(report.MasterReport))
            {
                // When a master report is set, items go into its ContentPlaceHolder if one exists,
                // otherwise into the body itself.
                if (body.ReportItems.FirstOrDefault(x => x is CustomReportItem { Type: "ContentPlaceHolder" }) is CustomReportItem customReportItem)
                    reportItems = customReportItem.ReportItems;
            }
            reportItems ??= body.ReportItems;
            reportItems.Add(component);
        }

        /// <summary>
        /// Adds report items with divided into sections logic.
        /// </summary>
        /// <param name="report">The report to add report items to.</param>
        /// <param name="reportItems">The report items to add.</param>
        internal static void AddReportItemsToDividedSections(Report report, IEnumerable<ReportItem> reportItems)
        {
            if (!reportItems.Any())
                return;
            // The n-th item goes to the n-th section or page, so the report needs at least as many
            // sections or pages as there are items.
            var i = 0;
            foreach (var reportItem in reportItems)
            {
                AddReportItemToSectionByIndex(i, reportItem, report);
                i++;
            }
        }

        private static void AddReportItemToSectionByIndex(int index, ReportItem reportItem, Report report)
        {
            var fixedPage = GetFixedPage(report);
            if (fixedPage == null)
            {
                report.ReportSections[index].Body.ReportItems.Add(reportItem);
                return;
            } //to use for legacy rdl page reports
            if (fixedPage.Pages.Count <= 0)
                return;
            fixedPage.Pages[index].ReportItems.Add(reportItem);
        }

        /// <summary>
        /// Applies Page settings height deduction with divided into sections logic.
        /// </summary>
        /// <remarks>
        /// This method deducts the height of specific elements (such as a report title section and a page information section)
        /// from the total report height based on the provided page settings. This adjustment is necessary when these elements
        /// are added to dedicated sections within the report, ensuring the main content area correctly accounts for the space
        /// occupied by these sections. The method modifies and returns the remaining height to ensure proper allocation of space
        /// for the report's primary sections, considering the displayed optional headers and footers.
        /// </remarks>
        /// <param name="reportHeight"> The total height of the report initially allocated for all sections.</param>
        /// <param name="pageSettings"> Configuration settings that specify the visibility of certain optional report elements,
        /// such as the report name on the title section and page information on the footer.
        /// </param>
        /// <returns>The updated height available for the main report sections after accounting for potential header and footer areas.</returns>
        internal static Length ApplyPageSettingsHeightDeduction(Length reportHeight, ViewModels.PageSettings pageSettings)
        {
            if (pageSettings == null)
                return reportHeight;
            if (pageSettings.ShowReportName) // deduction for the report name section
                reportHeight -= Constants.InformationTextBoxHeight + Constants.InformationTextBoxHeight +
                              Constants.InformationTextBoxHeight;
            if (pageSettings.ShowCurrentDate || pageSettings.ShowPageNumbers)  // deduction for the page information section
                reportHeight -= Constants.InformationTextBoxHeight + Constants.InformationTextBoxHeight;
            return reportHeight;
        }

        internal static Length CalculateTopOffset(ViewModels.ReportWizardReportType reportType, ViewModels.PageSettings pageSettings)
        {
            // Only Page reports are moved down below the report name; other report types start at
            // the top.
            if (reportType == ViewModels.ReportWizardReportType.Page && pageSettings?.ShowReportName==true)
                return Constants.InformationTextBoxHeight + Constants.InformationTextBoxHeight + Constants.InformationTextBoxHeight;
            return new Length(0, Length.Unit.Inches);
        }

        internal static Length CalculateLeftOffset()
        {
            return new Length(0, Length.Unit.Inches);
        }
    }
}
