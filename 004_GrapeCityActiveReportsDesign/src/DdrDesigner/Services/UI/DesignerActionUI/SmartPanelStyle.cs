/*
 * Smart panel presentation style, Default or DocumentView.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    internal enum SmartPanelStyle
    {
        Default,
        DocumentView
    }
}
