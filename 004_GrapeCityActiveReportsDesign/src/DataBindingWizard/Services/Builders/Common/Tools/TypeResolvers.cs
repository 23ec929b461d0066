/*
 * Maps wizard alignment and format choices to the text that is written into a text box style.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.Tools
{
    internal static class TypeResolvers
    {
        /// <summary>
        /// Produces the style alignment names. Any enum value not listed, such as a default or
        /// general setting, gives an empty string.
        /// </summary>
        internal static string CreateAlignmentExpression(AlignmentType alignmentType)
        {
            var value = string.Empty;

            switch (alignmentType)
            {
                case AlignmentType.Right:
                    value = "Right";
                    break;
                case AlignmentType.Left:
                    value = "Left";
                    break;
                case AlignmentType.Justify:
                    value = "Justify";
                    break;
                case AlignmentType.Center:
                    value = "Center";
                    break;
            }

            return value;
        }

        /// <summary>
        /// These are standard .NET format strings. "g15" is general with up to 15 significant
        /// digits, "d" is short date, "c2" is currency with two decimals, "n2" is a grouped number
        /// with two decimals, and "p2" is a percent with two decimals, shown times 100. An unlisted
        /// value gives an empty format.
        /// </summary>
        internal static string CreateFormatExpression(FormatType formatType)
        {
            var value = string.Empty;

            switch (formatType)
            {
                case FormatType.General:
                    value = "g15";
                    break;
                case FormatType.Date:
                    value = "d";
                    break;
                case FormatType.Currency:
                    value = "c2";
                    break;
                case FormatType.Number:
                    value = "n2";
                    break;
                case FormatType.Percent:
                    value = "p2";
                    break;
            }

            return value;
        }
    }
}
