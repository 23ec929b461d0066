/*
 * Measures and fills the printable area of a report whose layout is either section-based or a
 * fixed page. Each measuring or adding method first looks for a FixedPage among the body's items.
 * When one exists it works on that layout's first page; otherwise it uses the first report
 * section. A FixedPage with no pages yields a zero length, or Length.Empty for the left margin,
 * and makes AddReportItemToReportBody do nothing. The offset methods give where generated content
 * starts inside that area.
 */
using ARDataBindingWizard = GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.PageReportModel;
using System.Linq;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ReportLayoutHelper
    {
        /// <summary>
        /// Fixed-page width is the page width minus both side margins; for example, 8.5in with 1in
        /// margins gives 6.5in. Section-based reports return the section width unchanged.
        /// </summary>
        internal static Length CalculateReportWorkspaceWidth(GrapeCity.ActiveReports.PageReportModel.Report report)
        {
            var fixedPage = GetFixedPage(report);

            if (fixedPage == null)
            {
                return report.ReportSections[0].Width;
            }

            if (fixedPage.Pages.Count <= 0)
            {
                return new Length(0, Length.Unit.Inches);
            }

            var page = fixedPage.Pages[0];
            return page.Width - page.LeftMargin - page.RightMargin;
        }

        internal static Length GetReportTopMargin(Report report)
        {
            var fixedPage = GetFixedPage(report);

            if (fixedPage == null)
            {
                return report.ReportSections[0].Page.TopMargin;
            }

            if (fixedPage.Pages.Count <= 0)
            {
                return new Length(0, Length.Unit.Inches);
            }

            var page = fixedPage.Pages[0];

            return page.TopMargin;
        }

        internal static Length GetReportLeftMargin(Report report)
        {
            var fixedPage = GetFixedPage(report);

            if (fixedPage == null)
            {
                return report.ReportSections[0].Page.LeftMargin;
            }

            if (fixedPage.Pages.Count <= 0)
            {
                return Length.Empty;
            }

            var page = fixedPage.Pages[0];

            return page.LeftMargin;
        }

        /// <summary>
        /// Section-based reports use the body height, while fixed pages subtract the top and bottom
        /// margins from the page height.
        /// </summary>
        internal static Length CalculateReportWorkspaceHeight(Report report)
        {
            var fixedPage = GetFixedPage(report);

            if (fixedPage == null)
            {
                return report.ReportSections[0].Body.Height;
            }

            if (fixedPage.Pages.Count <= 0)
            {
                return new Length(0, Length.Unit.Inches);
            }

            var page = fixedPage.Pages[0];
            return page.Height - (page.TopMargin + page.BottomMargin);
        }

        /// <summary>
        /// Returns null when the report has no body, no item list or no FixedPage item; only the
        /// first FixedPage is used.
        /// </summary>
        internal static FixedPage GetFixedPage(Report report)
        {
            var reportBody = report.Body?.ReportItems?.FirstOrDefault(item => item is FixedPage);

            return reportBody as FixedPage;
        }

        internal static void AddReportItemToReportBody(GrapeCity.ActiveReports.PageReportModel.Report report, GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem)
        {
            var fixedPage = GetFixedPage(report);

            if (fixedPage == null)
            {
                report.ReportSections[0].Body.ReportItems.Add(reportItem);
                return;
            }

            if (fixedPage.Pages.Count <= 0)
            {
                return;
            }

            fixedPage.Pages[0].ReportItems.Add(reportItem);
        }

        /// <summary>
        /// Reserves three information text box heights, 0.75 inch in total, only for Page-type
        /// reports that show the report name; every other case starts at zero.
        /// </summary>
        internal static Length CalculateTopOffset(ARDataBindingWizard.ViewModels.ReportWizardReportType reportType, PageSettingsModel pageSettings)
        {
            if (reportType == ARDataBindingWizard.ViewModels.ReportWizardReportType.Page && pageSettings != null && pageSettings.ShowReportName)
            {
                return ReportDefaults.InformationTextBoxHeight + ReportDefaults.InformationTextBoxHeight + ReportDefaults.InformationTextBoxHeight;
            }

            return new Length(0, Length.Unit.Inches);
        }

        internal static Length CalculateLeftOffset()
        {
            return new Length(0, Length.Unit.Inches);
        }
    }
}
