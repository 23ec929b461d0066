/*
 * Styles a grouping summary cell, dropping the number format when a count is included.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using GroupingColumnSettings = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.ColumnSettings;
    internal static class SummaryStyler
    {
        static internal void ApplySummaryStyle(GroupingColumnSettings viewModel, GrapeCity.ActiveReports.PageReportModel.TextBox detailCell)
        {
            // With IncludeCount, only the alignment expression is applied and the format is empty;
            // otherwise alignment and format are applied together.
            if (viewModel.IncludeCount)
                TextBoxStyleApplier.ApplyStylesToTextBox(StyleExpressionFormatter.CreateAlignmentExpression(viewModel.AlignmentType), string.Empty, detailCell);
            else
                TextBoxStyleApplier.ApplyStylesToTextBox((viewModel.AlignmentType, viewModel.FormatType), detailCell);
        }
    }
}
