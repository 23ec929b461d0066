/*
 * Three print dialog looks; Advanced, listed first, is the default value.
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
