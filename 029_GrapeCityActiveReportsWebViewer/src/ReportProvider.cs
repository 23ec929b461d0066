using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Web.Viewer.Internal;
using GrapeCity.ActiveReports.Web.Viewer.Services;
using System.IO;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Web.Viewer
{
	/// <summary>
	/// Gets the stream of report by report identifier.
	/// </summary>
	/// <param name="reportId">The report identifier.</param>
	public delegate Stream GetReportFn(string reportId);

	/// <summary>
	/// Gets the descriptor of report by report identifier.
	/// </summary>
	/// <param name="reportId">The report identifier.</param>
	public delegate ReportDescriptor GetReportDescriptorFn(string reportId);

	/// <summary>
	/// Gets the stream of specified resource.
	/// </summary>
	/// <param name="resource">The resource information.</param>
	public delegate Stream GetResourceFn(ResourceInfo resource);
}
