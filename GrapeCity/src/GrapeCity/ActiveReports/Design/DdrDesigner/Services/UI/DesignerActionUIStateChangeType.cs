/*
 * Kinds of designer action UI state change: Show, Hide or Refresh.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

public enum DesignerActionUIStateChangeType
{
	Show,
	Hide,
	Refresh
}
