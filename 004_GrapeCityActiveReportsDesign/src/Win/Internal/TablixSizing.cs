/*
 * Supplies default sizes for a wizard-built tablix and works out how tall it may be within the
 * report's usable workspace. For page reports, the space above the tablix and the page-setting
 * deduction are subtracted, and an invalid result falls back to Length.Empty. The row-based
 * overload measures in twips and enforces a minimum row height. It caps the total at the workspace
 * height and rounds the result down to a whole number of equal rows.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class TablixSizing
    {
        internal static Length GetDefaultWidth() => new Length(5.0, Length.Unit.Inches);

        internal static Length GetDefaultHeight() => new Length(7.4000000953674316, Length.Unit.Millimeters);

        /// <summary>
        /// For page reports the space is reduced by the top offset before the page-setting
        /// deduction; other report types use the full workspace height.
        /// </summary>
        internal static Length CalculateTablixHeight(
          ReportWizardReportType reportType,
          PageLayoutSettings pageSettings)
        {
            Length reportWorkspaceHeight = ReportLayoutHelper.CalculateReportWorkspaceHeight(pageSettings);
            if (reportType == ReportWizardReportType.Page)
            {
                reportWorkspaceHeight -= ReportLayoutHelper.CalculateTopOffset(reportType, pageSettings);
                reportWorkspaceHeight = ReportLayoutHelper.ApplyPageSettingsHeightDeduction(reportWorkspaceHeight, pageSettings);
            }
            if (!reportWorkspaceHeight.IsValid)
                reportWorkspaceHeight = Length.Empty;
            return reportWorkspaceHeight;
        }

        private static Length CalculateTablixHeight(int reportWorkspaceHeight, int rows, int height)
        {
            float defaultRowHeight = ReportDefaults.RowHeight.ToTwips();
            // Integer division sets the row height, e.g. 3000 twips over 4 rows gives 750. It
            // falls back to the default row height when either input is zero and never goes below
            // it.
            float rowHeight = height == 0 || rows == 0 ? defaultRowHeight : (float)(height / rows);
            if (rowHeight < defaultRowHeight)
                rowHeight = defaultRowHeight;
            // The total is then capped at the workspace, so 4 rows of 750 against a workspace of
            // 2000 gives 2000.
            float totalHeight = (float)(rows * (int)rowHeight);
            if ((double)totalHeight > (double)reportWorkspaceHeight)
                totalHeight = (float)reportWorkspaceHeight;
            return Length.FromTwips(totalHeight, Length.Unit.Inches);
        }

        internal static Length CalculateTablixHeight(Report report, Tablix tablix, int columnLevelsCount, int rowsCount, ReportWizardReportType reportType, PageLayoutSettings pageSettings, Length tablixHeight, out Length rowHeight)
        {
            Length reportWorkspaceHeight = ReportLayoutHelper.CalculateReportWorkspaceHeight(report);
            if (reportType == ReportWizardReportType.Page)
            {
                reportWorkspaceHeight -= ((ReportItem)tablix).Top;
                reportWorkspaceHeight = ReportLayoutHelper.ApplyPageSettingsHeightDeduction(reportWorkspaceHeight, pageSettings);
            }
            if (!reportWorkspaceHeight.IsValid)
                reportWorkspaceHeight = Length.Empty;
            // Column header levels count as rows alongside the data rows.
            int rows = columnLevelsCount + rowsCount;
            Length cappedHeight = TablixSizing.CalculateTablixHeight((int)reportWorkspaceHeight.ToTwips(), rows, (int)tablixHeight.ToTwips());
            // The capped height is split evenly with integer twips, e.g. 2000 over 3 rows gives
            // 666, and the returned height becomes 3 × 666 = 1998. When the row height comes out
            // zero or undefined, the capped height is returned unchanged.
            rowHeight = Length.FromTwips((float)(rows > 0 ? (int)cappedHeight.ToTwips() / rows : 0), Length.Unit.Inches);
            if (rowHeight.IsZero || rowHeight.IsUndefined) return cappedHeight;
            return Length.Multiply(rowHeight, (float)rows);
        }
    }
}
