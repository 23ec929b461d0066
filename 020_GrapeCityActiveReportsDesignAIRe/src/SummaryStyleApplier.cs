/*
 * Styles a summary text box from its column settings, choosing between two TextBoxStyling
 * overloads by the IncludeCount flag.
 */
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts;

internal static class SummaryStyleApplier
{
    internal static void ApplySummaryStyle(ColumnSettings columnSettings, TextBox textBox)
    {
        // With IncludeCount set, only the alignment expression is applied and the column's format
        // type is not passed on.
        if (columnSettings.IncludeCount)
        {
            TextBoxStyling.ApplyStylesToTextBox(StyleExpressions.CreateAlignmentExpression(columnSettings.AlignmentType), string.Empty, textBox);
        }
        else
        {
            TextBoxStyling.ApplyStylesToTextBox((columnSettings.AlignmentType, columnSettings.FormatType), textBox);
        }
    }
}
