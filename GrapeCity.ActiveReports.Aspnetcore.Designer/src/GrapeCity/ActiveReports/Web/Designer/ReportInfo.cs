using GrapeCity.ActiveReports.Web.Viewer;

namespace GrapeCity.ActiveReports.Web.Designer
{
	/// <summary>
	/// A report in the designer's report store, as IReportStore.ListReports lists it (declared nowhere: written from
	/// ReportDesignService and ReportInfoJsonConverter, which read these members).
	/// </summary>
	public class ReportInfo
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public ReportType ReportType { get; set; }
		public RdlSubtype? RdlSubtype { get; set; }
	}
}
