/*
 * Smart panel outcome; Canceled is zero, so the default value means canceled.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    internal enum SmartPanelResult
    {
        Canceled,
        Accepted
    }
}
