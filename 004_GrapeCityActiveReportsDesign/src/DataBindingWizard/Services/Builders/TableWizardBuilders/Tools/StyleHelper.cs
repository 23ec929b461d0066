/*
 * Applies a column's alignment, and its format type unless the column shows a count, to the text
 * box of a table summary cell.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.Tools.TypeResolvers;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.Tools
{
    internal  static class StyleHelper
    {
        internal static void ApplySummaryStyle(ColumnSettings columnSettings, TextBox textBox)
        {
            // For count columns only the alignment expression is applied, with an empty string in
            // place of the column's format type; other columns pass alignment and format type
            // together as one pair.
            if (columnSettings.IncludeCount)
            {
                StyleTools.ApplyStylesToTextBox(CreateAlignmentExpression(columnSettings.AlignmentType), string.Empty, textBox);
            }
            else
            {
                StyleTools.ApplyStylesToTextBox(
                    (columnSettings.AlignmentType, columnSettings.FormatType),
                    textBox);
            }
        }
    }
}
