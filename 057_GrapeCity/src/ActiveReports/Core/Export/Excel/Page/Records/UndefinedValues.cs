namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal static class UndefinedValues
    {
        // using the same value as XlConstants.
        public const int Undefined = -4142;
    }
}
