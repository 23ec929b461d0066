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
		RdlDataSnapshot,
		// The designer middleware's (049) names for the same types: the stored report (Rdlx, its JSON form, the master,
		// Rpx) and the designer's side of it (Rdl, Rdl_json, Spx); and a Visual Basic section report.
		Rdlx = RdlXml,
		Rdl = RdlXml,
		Rdlx_json = RdlJson,
		Rdl_json = RdlJson,
		RdlxMaster = RdlMasterXml,
		MslMaster = RdlMasterXml,
		CppMaster = RdlMasterJson,
		Rpx = RpxXml,
		Spx = RpxXml,
		VbRpx = RdlDataSnapshot + 1
	}
}
