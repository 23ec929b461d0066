/*
 * Identifies which chart smart panel page to open; HomePage is the zero default.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal enum SmartPanelTargetPage
    {
        HomePage,
        ActionPage,
        FiltersPage,
        EncodingActionPage,
        InteractiveFiltersPage
    }
}
