/*
 * One version constant with the same literal as ChartVersion.Version, kept as a separate copy.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
	internal static class ChartWinVersion
	{
		public const string Version = "18.0.5.0";
	}
}
