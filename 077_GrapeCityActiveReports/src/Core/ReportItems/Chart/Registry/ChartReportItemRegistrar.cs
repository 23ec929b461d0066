using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Registry
{
	/// <summary>
	/// Registers the chart report item before a report is loaded, saved or rendered (PageReport's
	/// type initializer, the importers, the web services). The page report model reads, writes and
	/// renders its chart item (PageReportModel.DV.Chart, the "dvchart" JSON type) itself; what is left
	/// to register is the chart engine's plugins, which its type initializer puts into the default
	/// plugin collection once per AppDomain, however often Register is called.
	/// </summary>
	public static class ChartReportItemRegistrar
	{
		public static void Register()
		{
			RuntimeHelpers.RunClassConstructor(typeof(FlexDV).TypeHandle);
		}
	}
}
