/*
 * Applies the default text styling to text boxes that the tablix wizard builds. Header cells are
 * centred with no format. Group header cells are also centred, and they get a format expression
 * only when the group's value is a date; every other format type gets an empty format.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.PageReportModel;
using BuilderTools = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TablixWizardBuilders.Tools
{
    internal static class TablixStyles
    {
        /// <summary>
        /// A null text box is ignored, so callers can pass cells that may not exist.
        /// </summary>
        internal static void ApplyDefaultHeaderStyle(TextBox textBox)
        {
            if (textBox == null)
            {
                return;
            }

            StyleTools.ApplyStylesToTextBox(textAlign: "Center", format: string.Empty, textBox);
        }

        internal static void ApplyDefaultGroupHeaderStyle(TextBox textBox, GroupValue groupValue)
        {
            if (textBox == null)
            {
                return;
            }

            // Only dates get a format expression; every other format type is left unformatted.
            var formatExpression = groupValue.FormatType == FormatType.Date
                ? BuilderTools.TypeResolvers.CreateFormatExpression(groupValue.FormatType)
                : string.Empty;

            StyleTools.ApplyStylesToTextBox(textAlign: "Center", formatExpression, textBox);
        }
    }
}
