/*
 * Turns wizard column choices into the alignment names and .NET format strings stored in report
 * styles. Any value not listed yields an empty string.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal static class ColumnFormatting
{
	internal static string CreateAlignmentExpression(AlignmentType alignmentType)
	{
        return alignmentType switch
        {
            AlignmentType.Right => "Right",
            AlignmentType.Left => "Left",
            AlignmentType.Justify => "Justify",
            AlignmentType.Center => "Center",
            _ => string.Empty,
        };
    }

	internal static string CreateFormatExpression(FormatType formatType)
	{
        // These are standard .NET format strings. g15 is general format with up to 15 significant
        // digits, c2, n2 and p2 give two decimals, and d is the short date pattern.
        return formatType switch
        {
            FormatType.General => "g15",
            FormatType.Date => "d",
            FormatType.Currency => "c2",
            FormatType.Number => "n2",
            FormatType.Percent => "p2",
            _ => string.Empty,
        };
    }
}
