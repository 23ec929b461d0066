/*
 * Applies centered alignment to header text boxes through TextBoxStyleHelper2, adding a date
 * format only for date-typed group headers. Null text boxes are ignored.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Represents a class to manage the behaviors of the <see cref="GrapeCity.ActiveReports.PageReportModel.TextBox" />.
    /// </summary>
    internal static class TextBoxStyleHelper
    {
        internal static void ApplyDefaultHeaderStyle(TextBox? textBox)
        {
            if (textBox is null)
            {
                return;
            }
            // Plain headers get center alignment with an empty format.
            TextBoxStyleHelper2.ApplyStylesToTextBox("Center", string.Empty, textBox);
        }

        internal static void ApplyDefaultGroupHeaderStyle(TextBox? textBox, GroupDefinition groupValue)
        {
            if (textBox is null)
            {
                return;
            }
            // Only the Date format type produces a format expression; every other type passes an
            // empty format.
            var format = groupValue.FormatType == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.FormatType.Date ?
                ColumnFormatting.CreateFormatExpression(groupValue.FormatType) :
                string.Empty;
            TextBoxStyleHelper2.ApplyStylesToTextBox("Center", format, textBox);
        }
    }
}
