using System.IO;

namespace GrapeCity.ActiveReports.Web.Viewer
{
	/// <summary>
	/// Provides the resources for report like fonts/embedded images.
	/// </summary>
	public interface IReportResourceProvider
	{
		/// <summary>
		/// Gets the stream of specified resource.
		/// </summary>
		/// <param name="resource">Resource information.</param>
		Stream GetResource(ResourceInfo resource);
	}
}
