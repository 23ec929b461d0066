/*
 * Gives a header text box centered alignment with an empty format; a null box is ignored.
 */
using GrapeCity.ActiveReports.Rdl.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class TextBoxStyler
    {
        static internal void ApplyDefaultHeaderStyle(GrapeCity.ActiveReports.PageReportModel.TextBox textBox)
        {
            if (textBox is null)
                return;

            TextBoxStyleApplier.ApplyStylesToTextBox("Center", string.Empty, textBox);
        }
    }
}
