/*
 * Exposes the parameter collection and a call that refreshes its data.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
	public interface IReportParametersManager
	{
		ParameterCollection Parameters { get; }
		void RefreshParameterData();
	}
}
