using GrapeCity.ActiveReports.Rendering.IO;

namespace GrapeCity.ActiveReports.Web.Viewer
{
	/// <summary>
	/// Format of a report definition as the viewer receives it.
	/// </summary>
	public enum ReportType
	{
		RdlXml,
		RdlMasterXml,
		RdlJson,
		RdlMasterJson,
		RpxXml,
		RpxJson,
		/// <summary>
		/// This is a legacy format only supported in SOLDENIX Viewer for ASP.NET(Windows). 
		/// Please regenerate the report in another format supported in SOLDENIX Viewer for ASP.NET.
		/// </summary>
		Rdf,
		/// <summary>
		/// A report stored as previously processed data rather than as a definition to run.
		/// </summary>
		RdlDataSnapshot
	}
}
