/*
 * Report kinds the designer handles, numbered 0 to 4, and kinds of UI string, from ButtonText to
 * LocCanonicalName.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner
{
    internal enum ReportType
    {
        Cpl = 0,
        Master = 1,
        Fpl = 2,
        CplMultiSection = 3,
        CplDashboard = 4
    }

    internal enum StringType
    {
        ButtonText = 0,
        ToolTipText = 1,
        MenuText = 2,
        CommandName = 3,
        CanonicalName = 4,
        LocCanonicalName = 5
    }
}
