/*
 * Export output formats plus Snapshot; Rdf is first, so default(ExportType) is Rdf.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
    internal enum ExportType
    {
        Rdf,
        Image,
        Pdf,
        Html,
        Word,
        Xls,
        Xml,
        Csv,
        Json,
        ExcelTD,
        Txt,

        Snapshot
    }
}
