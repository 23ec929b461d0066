/*
 * Handler signature for smart panel completion, which passes a sender and event arguments.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

internal delegate void SmartPanelCompletedEventHandler(object sender, SmartPanelCompletedEventArgs e);
