/*
 * How a smart panel closed: Canceled, which is 0 and the default, or Accepted.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

internal enum SmartPanelResult
{
	Canceled,
	Accepted
}
