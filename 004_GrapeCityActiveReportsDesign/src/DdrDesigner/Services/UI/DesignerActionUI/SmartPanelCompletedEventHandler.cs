/*
 * Handler signature for smart panel completion, taking the sender and completion args.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    internal delegate void SmartPanelCompletedEventHandler(
        object sender,
        SmartPanelCompletedEventArgs e);
}
