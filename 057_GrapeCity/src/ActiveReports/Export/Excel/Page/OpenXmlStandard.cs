/*
 * The two Open XML conformance classes: Strict is 0 and Transitional is 1.
 */
namespace GrapeCity.ActiveReports.Export.Excel.Page
{
    public enum OpenXmlStandard
    {
        Strict,
        Transitional
    }
}
