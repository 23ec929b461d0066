using System.IO;

namespace GrapeCity.ActiveReports.Web.Viewer
{
	/// <summary>
	/// Defines the interface for retrieving reports.
	/// </summary>
	public interface IReportProvider
	{
		/// <summary>
		/// Gets the stream of specified report.
		/// </summary>
		/// <param name="reportId">Report identifier.</param>
		Stream GetReport(string reportId);

		/// <summary>
		/// Gets the report descriptor of the specified report.
		/// </summary>
		/// <param name="reportId">Report identifier.</param>
		ReportDescriptor GetReportDescriptor(string reportId);
	}
}
