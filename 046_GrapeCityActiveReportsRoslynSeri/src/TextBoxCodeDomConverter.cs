/*
 * Extends the shared control converter for text boxes by giving Padding a default of
 * PaddingEx.Empty; the manager uses Instance only for the exact TextBox type.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
    internal sealed class TextBoxCodeDomConverter : ARControlDomConverter
    {
        public static TextBoxCodeDomConverter Instance = new TextBoxCodeDomConverter();

        protected override bool GetDefaultValue(
            PropertyDescriptor property,
            out object? result)
        {
            // Padding answers true with PaddingEx.Empty without asking the base; every other
            // property uses the base lookup.
            if (property.Name == "Padding")
            {
                result = PaddingEx.Empty;
                return true;
            }

            return base.GetDefaultValue(property, out result);
        }
    }
}
