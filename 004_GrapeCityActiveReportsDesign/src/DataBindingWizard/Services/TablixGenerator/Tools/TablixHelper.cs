/*
 * Works out the size of a matrix (tablix) control in the same way as the table helpers, with
 * defaults of 5 inches by 7.4 centimeters. The height helpers start from the workspace height and,
 * for page reports, subtract the top offset (or the tablix's top) and the page deduction. An
 * invalid result is replaced with an empty length; unlike the table version, a negative height is
 * kept. The detailed overload counts column header levels and data rows together and splits the
 * requested height into rows no lower than the default row height. It caps the total at the
 * available height and returns a total that is an exact multiple of the row height.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Helpers;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TablixGenerator.Tools
{
    using PageSettings = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettings;
    internal static class TablixHelper
    {
        /// <summary>
        /// Returns width for new matrix control.
        /// </summary>
        internal static Length GetDefaultWidth() => new Length(5d, Length.Unit.Inches);

        /// <summary>
        /// Returns height for new matrix control.
        /// </summary>
        internal static Length GetDefaultHeight() =>
            new Length(7.4f, Length.Unit.Centimeters);

        /// <summary>
        /// Calculates height for new matrix control.
        /// </summary>
        /// <param name="reportType">Type of report.</param>
        /// <param name="pageSettings">Page settings.</param>
        internal static Length CalculateTablixHeight(ReportWizardReportType reportType, PageSettings pageSettings)
        {
            var reportHeight = ReportHelpers.CalculateReportWorkspaceHeight(pageSettings);

            if (reportType == ReportWizardReportType.Page)
            {
                reportHeight -= ReportHelpers.CalculateTopOffset(reportType, pageSettings);
                reportHeight = ReportHelpers.ApplyPageSettingsHeightDeduction(reportHeight, pageSettings);
            }

            // Only validity is checked here; a negative available height passes through unchanged.
            if (!reportHeight.IsValid)
                reportHeight = Length.Empty;

            return reportHeight;
        }

        /// <summary>
        /// Works in twips. The row height is height / rows by integer division, raised to the
        /// default row height when smaller or when either input is zero. The total is capped at the
        /// workspace height, and zero rows give a height of zero.
        /// </summary>
        private static Length CalculateTablixHeight(int reportWorkspaceHeight, int rows, int height)
        {
            float rowDefaultHeight = Constants.RowHeight.ToTwips();
            float tableRowHeight = height == 0 || rows == 0
                ? rowDefaultHeight
                : height / rows;

            if (tableRowHeight < rowDefaultHeight)
            {
                tableRowHeight = rowDefaultHeight;
            }

            var tableHeight = rows * (int) tableRowHeight;
            tableHeight = tableHeight > reportWorkspaceHeight ? reportWorkspaceHeight : tableHeight;
            return Length.FromTwips(tableHeight);
        }

        internal static Length CalculateTablixHeight(
            Report report, Tablix tablix, int columnLevelsCount, int rowsCount, ReportWizardReportType reportType,
            PageSettings pageSettings, Length tablixHeight, out Length rowHeight)
        {
            var reportHeight = ReportHelpers.CalculateReportWorkspaceHeight(report);

            if (reportType == ReportWizardReportType.Page)
            {
                reportHeight -= tablix.Top;
                reportHeight = ReportHelpers.ApplyPageSettingsHeightDeduction(reportHeight, pageSettings);
            }

            if (!reportHeight.IsValid)
                reportHeight = Length.Empty;

            // Column header levels take rows as well, so 2 column levels and 5 data rows make 7
            // rows.
            var rows = columnLevelsCount + rowsCount;
            var tablixInTwipsHeight =
                CalculateTablixHeight((int)reportHeight.ToTwips(), rows, (int)tablixHeight.ToTwips());

            // The capped total is split back into whole-twip rows, e.g. 5000 twips over 3 rows
            // gives 1666; with zero rows the row height is zero.
            rowHeight = Length.FromTwips(rows > 0 ? (int)tablixInTwipsHeight.ToTwips() / rows : 0);
            // Returning the row height times the row count keeps the total consistent with the row
            // height, e.g. 4998 rather than 5000; a zero or undefined row height returns the
            // capped total instead.
            return rowHeight.IsZero || rowHeight.IsUndefined
                ? tablixInTwipsHeight
                : Length.Multiply(rowHeight, rows);
        }
    }
}
