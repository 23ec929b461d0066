/*
 * User message severity: None at 0, then Warning, then Error.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

public enum MessageKind
{
	None,
	Warning,
	Error
}
