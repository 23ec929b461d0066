/*
 * Declares two internal enumerations: three report item kinds and four control languages.
 */
namespace GrapeCity.ActiveReports.AI.Web.Models
{
    internal enum ReportItemType
    {
        Table,
        Tablix,
        Chart
    };

    internal enum ControlLanguage
    {
        English,
        Japanese,
        Chinese,
        Korean
    }
}
