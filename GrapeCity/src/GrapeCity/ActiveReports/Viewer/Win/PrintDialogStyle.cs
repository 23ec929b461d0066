/*
 * Names three print dialog variants: Advanced, Standard and XpStyle.
 */
namespace GrapeCity.ActiveReports.Viewer.Win
{
	internal enum PrintDialogStyle
	{
		Advanced,
		Standard,
		XpStyle
	}
}
