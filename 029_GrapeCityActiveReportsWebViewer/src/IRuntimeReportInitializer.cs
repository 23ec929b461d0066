
namespace GrapeCity.ActiveReports.Web.Viewer
{
	/// <summary>
	/// Interface for objects that can retrieve report objects at runtime.
	/// </summary>
	public interface IRuntimeReportInitializer
	{
		/// <summary>
		/// Gets the report object.
		/// </summary>
		/// <param name="reportId">An identifier of the report.</param>
		/// <returns>Report object.</returns>
		object GetReport(string reportId);
	}
}
