/*
 * Works out a wizard table's total height and per-row height in twips, capped by the space the
 * report leaves free. The public overload finds the workspace height. For page reports it also
 * subtracts the table's top offset and room for the report name, date or page-number text boxes.
 * The private overload then shares the requested height evenly across rows, never below the
 * default row height.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class TableHeightCalculator
    {
        private static Length CalculateTableHeight(float workspaceHeight, Table table, int rowCount, int requestedHeight, out float rowHeight)
        {
            var defaultRowHeight = ReportDefaults.RowHeight.ToTwips();

            // Division here is integer division. For example, 1000 twips requested over 3 rows
            // gives 333, which is then raised to the default row height if smaller.
            rowHeight = requestedHeight == 0 || rowCount == 0 ? defaultRowHeight : requestedHeight / rowCount;

            if (rowHeight < defaultRowHeight)
            {
                rowHeight = defaultRowHeight;
            }

            // The total is the truncated row height times the row count (3 × 333 = 999), capped at
            // the available workspace height.
            float realHeight = rowCount * ((int)rowHeight);
            if (realHeight > workspaceHeight)
            {
                realHeight = workspaceHeight;
            }

            return Length.FromTwips(realHeight, Length.Unit.Inches);
        }

        internal static Length CalculateTableHeight(Report report, Table table, ReportWizardReportType reportType, PageSettingsModel pageSettings, Length requestedHeight, int rowCount, out Length rowHeight)
        {
            var wsh = ReportLayoutHelper.CalculateReportWorkspaceHeight(report);

            if (reportType == ReportWizardReportType.Page)
            {
                //Table is in body
                wsh -= table.Top;
                if (pageSettings != null)
                {
                    if (pageSettings.ShowReportName)
                    {
                        // A shown report name reserves three information text box heights.
                        wsh -= ReportDefaults.InformationTextBoxHeight + ReportDefaults.InformationTextBoxHeight + ReportDefaults.InformationTextBoxHeight;
                    }

                    if (pageSettings.ShowCurrentDate || pageSettings.ShowPageNumbers)
                    {
                        // Date and page numbers share space, so either or both reserve two
                        // heights.
                        wsh -= ReportDefaults.InformationTextBoxHeight + ReportDefaults.InformationTextBoxHeight;
                    }
                }
            }



            // An invalid or negative remaining height is replaced by Length.Empty before it is
            // converted to twips.
            if (!wsh.IsValid || wsh.ToInches() < 0)
            {
                wsh = Length.Empty;
            }

            float height;
            var res = CalculateTableHeight((float)(int)wsh.ToTwips(), table, rowCount, (int)requestedHeight.ToTwips(), out height);
            rowHeight = Length.FromTwips(height, Length.Unit.Inches);

            return res;
        }
    }
}
