/*
 * Smart panel style: Default or DocumentView.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

internal enum SmartPanelStyle
{
	Default,
	DocumentView
}
