/*
 * Works out the size of a table that the wizard creates. Fixed defaults are 5 inches wide by 7.4
 * centimeters high, and the size helper uses either these, a positive size from the caller, or the
 * full report workspace. The height helpers start from the workspace height of a report or of page
 * settings. For page reports they subtract the top offset (or the table's top) and the
 * page-settings deduction, and they fall back to an empty length when the result is invalid or
 * negative. The last overload also splits a requested height into equal rows no lower than the
 * default row height and caps the total at the available height.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Helpers;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

#pragma warning disable 162

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TableGenerator
{
    using PageSettings = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettings;
    internal static class TableHelpers
    {
        /// <summary>
        /// Returns width for new table control.
        /// </summary>
        internal static Length GetDefaultWidth() => new Length(5d, Length.Unit.Inches);

        /// <summary>
        /// Returns height for new table control.
        /// </summary>
        internal static Length GetDefaultHeight() =>
            new Length(7.4f, Length.Unit.Centimeters);

        /// <summary>
        /// Calculates height for new table control.
        ///
        /// Used the same algotithm as for Matrix.
        /// </summary>
        internal static Length CalculateTableHeight(Report report, ReportWizardReportType reportType, PageSettings pageSettings)
        {
            var reportHeight = ReportHelpers.CalculateReportWorkspaceHeight(report);

            if (reportType == ReportWizardReportType.Page)
            {
                // Only page reports lose the top offset and the page deduction; other report types
                // keep the full workspace height.
                reportHeight -= ReportHelpers.CalculateTopOffset(reportType, pageSettings);
                reportHeight = ReportHelpers.ApplyPageSettingsHeightDeduction(reportHeight, pageSettings);
            }

            // An invalid or negative height becomes Length.Empty, so no negative size is returned.
            if (!reportHeight.IsValid || reportHeight.ToInches() < 0)
                reportHeight = Length.Empty;

            return reportHeight;
        }

        /// <summary>
        /// Same steps as the overload above, but it starts from the page settings' workspace height
        /// when no report object is given.
        /// </summary>
        internal static Length CalculateTableHeight(ReportWizardReportType reportType, PageSettings pageSettings)
        {
            var reportHeight = ReportHelpers.CalculateReportWorkspaceHeight(pageSettings);

            if (reportType == ReportWizardReportType.Page)
            {
                reportHeight -= ReportHelpers.CalculateTopOffset(reportType, pageSettings);
                reportHeight = ReportHelpers.ApplyPageSettingsHeightDeduction(reportHeight, pageSettings);
            }

            if (!reportHeight.IsValid || reportHeight.ToInches() < 0)
                reportHeight = Length.Empty;

            return reportHeight;
        }

        internal static (Length Width, Length Height) CalculateTableSize(Report report, DesignSize? size, bool useDefaultSize)
        {
            if (useDefaultSize)
            {
                var defaultWidth = GetDefaultWidth();
                // Width and height fall back to the defaults independently; e.g. a size of 3 in by
                // 0 gives a table 3 in wide and 7.4 cm high.
                var tableWidth = size.HasValue && size.Value.Width > Length.Zero ? size.Value.Width : defaultWidth;

                var defaultHeight = GetDefaultHeight();
                var tableHeight = size.HasValue && size.Value.Height > Length.Zero ? size.Value.Height : defaultHeight;

                return (tableWidth, tableHeight);
            }

            // Without defaults the table takes the report's full workspace size, with no page-type
            // deduction.
            return (ReportHelpers.CalculateReportWorkspaceWidth(report), ReportHelpers.CalculateReportWorkspaceHeight(report));
        }

        /// <summary>
        /// All values are in twips. The row height is the requested height divided by the row
        /// count, raised to the default row height when it is smaller or when either input is zero.
        /// The total is the row count times the truncated row height, capped at the available
        /// height. E.g. 3001 twips over 4 rows gives 750 per row (integer division) and 3000 in
        /// total, provided the default row height is below 750.
        /// </summary>
        private static Length CalculateTableHeight(float reportHeight, Table table, int rowsCount, int height, out float rowHeight)
        {
            float rowDefaultHeight = Constants.RowHeight.ToTwips();
            rowHeight = height == 0 || rowsCount == 0 ? rowDefaultHeight : height / rowsCount;
            if (rowHeight < rowDefaultHeight)
                rowHeight = rowDefaultHeight;

            float tableHeight = rowsCount * (int)rowHeight;
            if (tableHeight > reportHeight)
                tableHeight = reportHeight;

            return Length.FromTwips(tableHeight);
        }

        internal static Length CalculateTableHeight(
            Report report, Table table, ReportWizardReportType reportType, PageSettings pageSettings, Length tableHeight, int rowsCount,
            out Length rowHeight)
        {
            var reportHeight = ReportHelpers.CalculateReportWorkspaceHeight(report);

            if (reportType == ReportWizardReportType.Page)
            {
                // Here the table's own top position is subtracted instead of the computed top
                // offset.
                reportHeight -= table.Top;
                reportHeight = ReportHelpers.ApplyPageSettingsHeightDeduction(reportHeight, pageSettings);
            }

            if (!reportHeight.IsValid || reportHeight.ToInches() < 0)
                reportHeight = Length.Empty;

            // The available and requested heights are truncated to whole twips before the split;
            // the resulting row height is returned through the out parameter.
            var tableInTwipsHeight = CalculateTableHeight(reportHeight: (int)(reportHeight.ToTwips()), table, rowsCount, (int)tableHeight.ToTwips(),
                out float height);

            rowHeight = Length.FromTwips(height);
            return tableInTwipsHeight;
        }
    }
}
