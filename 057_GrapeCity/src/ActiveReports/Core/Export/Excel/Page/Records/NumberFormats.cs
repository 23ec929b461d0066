/*
 * Shared number-format strings: Excel's General format and "@", the text format.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal static class NumberFormats
    {
        public const string GeneralNumberFormat = "General";
        public const string TextFormat = "@";
    }
}
