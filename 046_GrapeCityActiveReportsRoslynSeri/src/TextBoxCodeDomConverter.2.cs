/*
 * Serializes TextBox controls through the shared control converter, but treats an empty padding as
 * the default Padding.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
    internal sealed class TextBoxCodeDomConverter : ARControlDomConverter
    {
        public static TextBoxCodeDomConverter Instance = new TextBoxCodeDomConverter();

        protected override bool GetDefaultValue(PropertyDescriptor property, out object result)
        {
            // With PaddingEx.Empty as the default, a text box whose padding is empty matches the
            // default, and other padding values differ from it.
            if (property.Name == "Padding")
            {
                result = PaddingEx.Empty;
                return true;
            }

            return base.GetDefaultValue(property, out result);
        }
    }
}
