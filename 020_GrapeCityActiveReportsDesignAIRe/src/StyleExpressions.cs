/*
 * Maps the alignment and format enums to the text values written into text box styles; any
 * unlisted enum value maps to an empty string.
 */
using GrapeCity.ActiveReports.Design.AI.Types;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    using DataRegionsBuilder = GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
    internal static class StyleExpressions
    {
        internal static string CreateAlignmentExpression(DataRegionsBuilder.AlignmentType alignmentType)
        {
            switch (alignmentType)
            {
                case DataRegionsBuilder.AlignmentType.Right:
                    return "Right";
                case DataRegionsBuilder.AlignmentType.Left:
                    return "Left";
                case DataRegionsBuilder.AlignmentType.Justify:
                    return "Justify";
                case DataRegionsBuilder.AlignmentType.Center:
                    return "Center";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// These are .NET standard format strings: g15 is general with up to 15 significant digits
        /// and d is a short date. c2, n2 and p2 give currency, grouped number and percent with two
        /// decimals, so 0.125 under p2 shows as 12.50 % in the current culture's form.
        /// </summary>
        internal static string CreateFormatExpression(DataRegionsBuilder.FormatType formatType)
        {
            switch (formatType)
            {
                case DataRegionsBuilder.FormatType.General:
                    return "g15";
                case DataRegionsBuilder.FormatType.Date:
                    return "d";
                case DataRegionsBuilder.FormatType.Currency:
                    return "c2";
                case DataRegionsBuilder.FormatType.Number:
                    return "n2";
                case DataRegionsBuilder.FormatType.Percent:
                    return "p2";
                default:
                    return string.Empty;
            }
        }
    }
}
