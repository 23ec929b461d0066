/*
 * Styles a summary text box. A column that includes a count gets only its alignment, with an empty
 * format string. Other columns get both alignment and format type.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal;

using DataBindingWizard.ViewModels.Grouping.Columns;

internal static class SummaryStyling
{
    internal static void ApplySummaryStyle(ColumnSetting columnSettings, PageReportModel.TextBox textBox)
    {
        if (columnSettings.IncludeCount)
        {
            TextBoxStyleHelper2.ApplyStylesToTextBox(ColumnFormatting.CreateAlignmentExpression(columnSettings.AlignmentType), string.Empty, textBox);
        }
        else
        {
            TextBoxStyleHelper2.ApplyStylesToTextBox((columnSettings.AlignmentType, columnSettings.FormatType), textBox);
        }
    }
}
