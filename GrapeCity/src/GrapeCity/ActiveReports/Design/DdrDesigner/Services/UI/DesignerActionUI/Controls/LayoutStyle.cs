/*
 * Whether an edit control has no label or a label placed above it.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

internal enum LayoutStyle
{
	NoLabel,
	LabelAbove
}
