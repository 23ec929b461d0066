/*
 * One version string constant; the same literal is also written into the assembly names in
 * ChartAssemblyNames.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal static class ChartVersion
	{
		public const string Version = "18.0.5.0";
	}
}
