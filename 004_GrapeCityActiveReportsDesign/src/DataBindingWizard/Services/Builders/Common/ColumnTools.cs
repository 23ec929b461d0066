/*
 * Works out a default column width for wizard-built tables. The width comes either from an
 * explicit total width or from the report workspace width minus the left offset. That amount is
 * split evenly across the columns and clamped to a range. The result is returned as a Length in
 * inches.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Helpers;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common
{
    internal static class ColumnTools
    {
        /// <summary>
        /// Lower clamp in twips: 0.25 in is 360 twips at 1440 twips per inch.
        /// </summary>
        private static int MinWidth = (int)new Length(0.25, Length.Unit.Inches).ToTwips();

        /// <summary>
        /// Upper clamp in twips: 1 in is 1440 twips. It applies only when the caller asks for a
        /// maximum.
        /// </summary>
        private static int MaxWidth = (int)new Length(1, Length.Unit.Inches).ToTwips();

        internal static Length CalculateColumnWidth(Report report, Length leftOffset, int columnsCount, Length initialSize, bool limitColumnMaxSize = false)
        {
            // A zero or negative count would divide by zero or give a negative width, so it
            // returns Length.Empty instead.
            if (columnsCount <= 0)
                return Length.Empty;

            var left = leftOffset.ToTwips();
            var calculatedWidth = (Length.Empty).ToTwips();
            var workspaceWidthTwips = ReportHelpers.CalculateReportWorkspaceWidth(report).ToTwips();

            int columnWidthTwips;

            // With no usable initialSize the available workspace is shared out. Otherwise
            // initialSize is shared. For example, 3 in (4320 twips) over 4 columns gives 1080
            // twips (0.75 in), and 20 columns would give 216 twips, which the next step raises to
            // 360.
            if (initialSize.IsUndefined || initialSize.IsZero)
                columnWidthTwips = (int)((workspaceWidthTwips - left - calculatedWidth) / columnsCount);
            else
                columnWidthTwips = (int)(initialSize.ToTwips() / columnsCount);

            if (columnWidthTwips < MinWidth)
                columnWidthTwips = MinWidth;

            // For example, 4320 twips over 2 columns gives 2160 twips, which is cut to 1440 (1 in)
            // only when limitColumnMaxSize is true.
            if (limitColumnMaxSize)
                if (columnWidthTwips > MaxWidth)
                    columnWidthTwips = MaxWidth;

            return Length.FromTwips(columnWidthTwips, Length.Unit.Inches);
        }
    }
}
