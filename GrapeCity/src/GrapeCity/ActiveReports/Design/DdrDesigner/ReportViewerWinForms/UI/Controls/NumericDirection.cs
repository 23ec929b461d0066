/*
 * Step direction for a numeric value: Up is 0, the default, and Down is 1.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

internal enum NumericDirection
{
	Up,
	Down
}
