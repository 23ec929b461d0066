/*
 * Works out table dimensions for the wizard from the report workspace and page settings. The
 * height overloads start from the workspace height. For page reports they also deduct the space
 * above the table and the page-settings allowance, and they replace invalid or negative results
 * with Length.Empty. The row-based overload splits a requested height into rows no shorter than
 * the default row height and caps the total at the available height, working in whole twips.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class TableHeightCalculator
    {
        internal static Length GetDefaultWidth()
        {
            return new Length(5, Length.Unit.Inches);
        }

        internal static Length GetDefaultHeight()
        {
            return new Length(7.4f, Length.Unit.Centimeters);
        }

        internal static Length CalculateTableHeight(Report report, ReportWizardReportType reportType, PageLayoutSettings pageSettings)
        {
            var height = ReportLayoutHelper.CalculateReportWorkspaceHeight(report);

            // Only page reports lose the top offset and the page-settings deduction; other report
            // types keep the full workspace height.
            if (reportType == ReportWizardReportType.Page)
            {
                height -= ReportLayoutHelper.CalculateTopOffset(reportType, pageSettings);
                height = ReportLayoutHelper.ApplyPageSettingsHeightDeduction(height, pageSettings);
            }

            if (!height.IsValid || height.ToInches() < 0)
            {
                height = Length.Empty;
            }

            return height;
        }

        /// <summary>
        /// Follows the same steps as the overload above, but the workspace height comes from the
        /// page settings alone, with no Report.
        /// </summary>
        internal static Length CalculateTableHeight(ReportWizardReportType reportType, PageLayoutSettings pageSettings)
        {
            var height = ReportLayoutHelper.CalculateReportWorkspaceHeight(pageSettings);

            if (reportType == ReportWizardReportType.Page)
            {
                height -= ReportLayoutHelper.CalculateTopOffset(reportType, pageSettings);
                height = ReportLayoutHelper.ApplyPageSettingsHeightDeduction(height, pageSettings);
            }

            if (!height.IsValid || height.ToInches() < 0)
            {
                height = Length.Empty;
            }

            return height;
        }

        /// <summary>
        /// With defaults requested, each axis separately takes the supplied size when it is
        /// positive. For example, a width of 0 and a height of 3 inches give 5 inches by 3 inches.
        /// Without defaults, the report's whole workspace size is returned.
        /// </summary>
        internal static (Length width, Length height) CalculateTableSize(Report report, DesignSize? size, bool useDefaultSize)
        {
            if (useDefaultSize)
            {
                var defWidth = TableHeightCalculator.GetDefaultWidth();
                var width = size.HasValue && size.Value.Width > Length.Zero ? size.Value.Width : defWidth;
                var defHeight = TableHeightCalculator.GetDefaultHeight();
                var height = size.HasValue && size.Value.Height > Length.Zero ? size.Value.Height : defHeight;

                return ( width, height );
            }

            return ( ReportLayoutHelper.CalculateReportWorkspaceWidth(report), ReportLayoutHelper.CalculateReportWorkspaceHeight(report) );
        }

        private static Length CalculateTableHeight(float reportHeight, Table table, int rowsCount, int height, out float rowHeight)
        {
            var rowHeightDefault = ReportDefaults.RowHeight.ToTwips();
            // A requested height of 1440 twips over 4 rows gives 360 per row by integer division.
            // A zero height or zero rows fall back to the default row height.
            rowHeight = height == 0 || rowsCount == 0 ? rowHeightDefault : height / rowsCount;

            if (rowHeight < rowHeightDefault)
            {
                rowHeight = rowHeightDefault;
            }

            // The total is the row count times the truncated row height, capped at the available
            // report height.
            float tableHeight = rowsCount * (int)rowHeight;
            if (tableHeight > reportHeight)
            {
                tableHeight = reportHeight;
            }

            return Length.FromTwips(tableHeight, Length.Unit.Inches);
        }

        internal static Length CalculateTableHeight(
            Report report,
            Table table,
            ReportWizardReportType reportType,
            PageLayoutSettings pageSettings,
            Length tableHeight,
            int rowsCount,
            out Length rowHeight)
        {
            var reportHeight = ReportLayoutHelper.CalculateReportWorkspaceHeight(report);

            if (reportType == ReportWizardReportType.Page)
            {
                // Unlike the other overloads, this one subtracts the table's own Top rather than a
                // computed top offset.
                reportHeight -= table.Top;
                reportHeight = ReportLayoutHelper.ApplyPageSettingsHeightDeduction(reportHeight, pageSettings);
            }

            if (!reportHeight.IsValid || reportHeight.ToInches() < 0)
            {
                reportHeight = Length.Empty;
            }

            // Both heights are truncated to whole twips before the row split, and the per-row
            // result is converted back to a Length.
            var sizeH = TableHeightCalculator.CalculateTableHeight((float)(int)reportHeight.ToTwips(), table, rowsCount, (int)tableHeight.ToTwips(), out var rowHeightTwips);
            rowHeight = Length.FromTwips(rowHeightTwips, Length.Unit.Inches);

            return sizeH;
        }
    }
}
